export default {
  "Limited duration": "Durée limitée",
  "Session duration": "Durée de la session",
  "Advanced settings": "Réglages avancés",
  "Screen mode": "Mode d'affichage",
  "Reaction time": "Temps de réaction",
  "End phase time": "Temps de fin de phase",
  "Velocity top": "Vitesse haute",
  "Velocity bottom": "Vitesse basse",
  "Weight symmetry": "Symétrie du poids"
}